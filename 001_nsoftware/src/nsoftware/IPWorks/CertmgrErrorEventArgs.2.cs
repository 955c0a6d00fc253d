using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Information about errors.
	/// </summary>
	public class CertmgrErrorEventArgs : EventArgs {
    /// <summary>
    /// Kept for parity with the other event classes; no property here reads it.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// Zero is only the unset default; a raised error should carry the real code.
    /// </summary>
    internal int _ErrorCode = 0;
    /// <summary>
    /// The error code.
    /// </summary>
    public int ErrorCode { get {
      return _ErrorCode;
    } }

    internal string _Description = null;
    /// <summary>
    /// A description of the error.
    /// </summary>
    public string Description { get {
      return _Description;
    } }

  }
}
