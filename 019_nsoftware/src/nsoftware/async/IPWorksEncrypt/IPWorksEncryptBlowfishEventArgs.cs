namespace nsoftware.@async.IPWorksEncrypt {
  using System;
  
  /// <summary>
	/// The information passed as a parameter to the Error event of the Blowfish component.
	/// </summary>
	public class BlowfishErrorEventArgs : System.EventArgs {

		public int ErrorCode {
			get {return _ErrorCode;}
		}

		public String Description {
			get {return _Description;}
		}


		// Private instance variables.
		internal String Charset = null;
		/// <summary>
		/// Internal so only code in this assembly can set it; handlers see it read-only through
		/// ErrorCode.
		/// </summary>
		internal int _ErrorCode;
		internal String _Description;

		// Default constructor (so that derived classes don't have to create
		// a call to their base constructors).
		public BlowfishErrorEventArgs() {
			// Zero until the component assigns the real code before raising the event.
			_ErrorCode = 0;
		}
	}


	/// <summary>
	/// The information passed as a parameter to the Progress event of the Blowfish component.
	/// </summary>
	public class BlowfishProgressEventArgs : System.EventArgs {

		public long BytesProcessed {
			get {return _BytesProcessed;}
		}

		public int PercentProcessed {
			get {return _PercentProcessed;}
		}


		// Private instance variables.
		internal String Charset = null;
		/// <summary>
		/// Stored as long so byte counts past 2 GB do not overflow.
		/// </summary>
		internal long _BytesProcessed;
		internal int _PercentProcessed;

		// Default constructor (so that derived classes don't have to create
		// a call to their base constructors).
		public BlowfishProgressEventArgs() {
			// Both start at zero until the component fills them in before raising Progress.
			_BytesProcessed = (long)0;
			_PercentProcessed = 0;
		}
	}
}
