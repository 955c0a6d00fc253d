using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Passes information about the component state at the moment when the asynchronous operation has finished.
  /// </summary>
  public class PGPKeyManagerAsyncCompletedEventArgs : EventArgs {

    /// <summary>
    /// The completion code and description are set internally and exposed through read-only
    /// properties.
    /// </summary>
    internal int _ErrorCode;
    
    /// <summary>
    /// The completion code of the asynchronous operation.
    /// </summary>
    public int ErrorCode { get { return _ErrorCode; } }

    /// <summary>
    /// Holds the text explaining the completion state given by ErrorCode.
    /// </summary>
    internal string _Description;
    
    /// <summary>
    /// The detailed description of the completion state of the operation.
    /// </summary>
    public string Description { get { return _Description; } }
  }
}
