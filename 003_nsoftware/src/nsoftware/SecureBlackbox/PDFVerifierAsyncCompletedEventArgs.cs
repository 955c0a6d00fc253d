using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event data for completion of a background operation. Unlike the other args it has no Charset
	/// field.
	/// </summary>
	public class PDFVerifierAsyncCompletedEventArgs : EventArgs {
		/// <summary>
		/// An error code indicating the result of the operation. A value of 0 indicates success.
		/// </summary>
		internal int _ErrorCode;
		/// <summary>
		/// A text description of the result of the operation.
		/// </summary>
		internal string _Description;
	    /// <summary>
	    /// Zero means success. Any other value is a failure, explained in Description.
	    /// </summary>
	    public int ErrorCode {
	      get { return _ErrorCode; }
	    }
	    public string Description {
	      get { return _Description; }
	    }
	}
}
