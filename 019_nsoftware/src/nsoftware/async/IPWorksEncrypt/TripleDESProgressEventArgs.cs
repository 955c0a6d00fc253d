using System;

namespace nsoftware.@async.IPWorksEncrypt {
	/// <summary>
	/// 	Provides data for a progress event.
	/// </summary>
	/// <remarks>
	/// 	The BytesProcessed and PercentProcessed parameters provide information about the progress of the operation.
	/// </remarks>
	public class TripleDESProgressEventArgs : EventArgs {

        internal string Charset = null;
		
		/// <summary>
		/// A long lets byte counts go past int's limit of 2,147,483,647 (about 2 GB). A
		/// default-constructed instance reports 0 bytes and 0 percent.
		/// </summary>
		internal long _BytesProcessed = 0;
		internal int _PercentProcessed = 0;
        
        /// <summary>
		/// 	Initializes a new instance of the <see cref="TripleDESProgressEventArgs"/> class with default parameters.
		/// </summary>
        public TripleDESProgressEventArgs() {
		}
    
		/// <summary>
		/// 	Returns the number of bytes that have been processed.
		/// </summary>
		public long BytesProcessed {
			get {
				return this._BytesProcessed;
			}
		}
		/// <summary>
		/// 	Returns the current percentage of the total number of bytes that have been processed.
		/// </summary>
		public int PercentProcessed {
			get {
				return this._PercentProcessed;
			}
		}
	}
}
