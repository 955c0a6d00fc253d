using System;

namespace nsoftware.async.IPWorksEncrypt {
  /// <summary>
  /// Information about errors during hash calculation.
  /// </summary>
  /// <remarks>
  /// Information about errors detected during the hash calculation.
  /// </remarks>
  public class HashErrorEventArgs : EventArgs {
    /// <summary>
    /// These fields are set inside the assembly; callers see them only through the read-only
    /// properties.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    /// <summary>
    /// Stays null until a description is assigned.
    /// </summary>
    internal string _Description = null;

    /// <summary>
    /// <para>Returns the error code of the error that was encountered.</para>
    /// </summary>
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    /// <summary>
    /// <para>Returns the description of the error that was encountered.</para>
    /// </summary>
    public String Description {
      get {
        return _Description;
      }
    }
  }
}
