using System;

namespace nsoftware.@async.IPWorksEncrypt {
  /// <summary>
  ///   The event args object to be passed with ElGamalError events.
  /// </summary>
  ///<remarks>
  ///   This type is passed as an argument with the ElGamalError event. It contains the error code and description for
  ///the latest error that occurred.
  ///</remarks>
  public class ElGamalErrorEventArgs : System.EventArgs {
    /// <summary>
    /// Set only internally and not exposed to handlers.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    ///   The error code returned by the control.
    /// </summary>
    ///<remarks>
    ///   This property is set to the code resulting from the error or exception condition.
    ///</remarks>
    public int ErrorCode{
      get {
        return _ErrorCode;
      }
    }
    /// <summary>
    ///   A description of the latest error to be encountered.
    /// </summary>
    ///<remarks>
    ///   This property contains a description of the most recent error received by the control.
    ///</remarks>
    public string Description{
      get {
        return _Description;
      }
    }
    /// <summary>
    /// Zero until the raising code sets it, since the public properties are read-only.
    /// </summary>
    internal int _ErrorCode = 0;
    /// <summary>
    /// Stays null unless the raising code fills it in.
    /// </summary>
    internal string _Description = null;
    /// <summary>
    ///   The event args object to be passed with ElGamalError events.
    /// </summary>
    public ElGamalErrorEventArgs() {}
  }
  
}
