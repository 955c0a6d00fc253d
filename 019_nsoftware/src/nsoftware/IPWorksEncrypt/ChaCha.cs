using System;
using System.ComponentModel;
using nsoftware.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
	/// <summary>
	/// Public properties are read-only; the raising component fills the internal fields before the
	/// event fires.
	/// </summary>
	public class ChaChaErrorEventArgs : EventArgs {
	
	
		
		/// <summary>
		/// A code indicating the error.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }

		/// <summary>
		/// Text description of the error.
		/// </summary>
		public string Description { get { return _Description; } }

		/// <summary>
		/// Set by the raising component but read by no member here.
		/// </summary>
		internal string Charset = null;

		internal int _ErrorCode = 0;
		internal string _Description = null;

	}

	public class ChaChaProgressEventArgs : EventArgs {
	
		/// <summary>
		/// The total number of bytes conveyed thus far.
		/// </summary>
		public long BytesProcessed { get { return _BytesProcessed; } }

		/// <summary>
		/// The percentage of the file processed.
		/// </summary>
		public int PercentProcessed { get { return _PercentProcessed; } }

		internal string Charset = null;

		internal long _BytesProcessed = 0;
		internal int _PercentProcessed = 0;

	}

}
