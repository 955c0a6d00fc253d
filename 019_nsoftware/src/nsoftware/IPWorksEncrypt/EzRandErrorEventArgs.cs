using System;

namespace nsoftware.IPWorksEncrypt {
	// EzRandErrorEventArgs Class

	/// <summary>
	/// The event will be fired if information about errors during data delivery is available.
	///
	/// <para><b>Remarks:</b></para>
	/// 
	/// The Error event occurs when some exceptional event has occurred. The ErrorCode
	/// and Description parameters contain details describing the event.
	///
	/// </summary>
	public class EzRandErrorEventArgs: EventArgs {
		// ErrorCode

		/// <summary>
		/// An error code indicating the problem encountered.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// ErrorCode contains an error code indicating the problem that was encountered.
		///
		/// </summary>
		public int ErrorCode { 
			get { return _ErrorCode; }
		}
	
		// Description

		/// <summary>
		/// A human-readable description of the error.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Description contains a human-readable description of the error reported in ErrorCode.
		/// 
		/// </summary>
		public string Description { 
			get { return _Description; }
		}
		/// <summary>
		/// Unlike the EzCrypt event arguments, Charset here is a plain internal field with no
		/// public accessor.
		/// </summary>
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	
		/// <summary>
		/// The constructor is public, unlike the EzCrypt event argument classes, so code outside
		/// the assembly can create instances. The error fields stay at their defaults unless set
		/// internally.
		/// </summary>
		public EzRandErrorEventArgs() {}
	}
}
