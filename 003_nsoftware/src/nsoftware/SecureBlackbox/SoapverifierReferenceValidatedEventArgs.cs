using System;
namespace nsoftware.SecureBlackbox
{
  #region EventArg Classes

  /// <summary>
  /// Handlers get read-only properties; the backing fields are internal, so only this assembly can
  /// set them.
  /// </summary>
  public class SoapverifierReferenceValidatedEventArgs : EventArgs {
    internal string Charset = null;

    /// <summary>
    /// Returns the index of the reference.
    /// </summary>
    public int ReferenceIndex { get { return _ReferenceIndex; } }
    internal int _ReferenceIndex = 0;

    /// <summary>
    /// Returns the ID of the reference.
    /// </summary>
    public string ID { get { return _ID; } }
    internal string _ID = null;

    /// <summary>
    /// Returns the URI of the reference.
    /// </summary>
    public string URI { get { return _URI; } }
    internal string _URI = null;

    /// <summary>
    /// Returns the type of the reference.
    /// </summary>
    public string RefType { get { return _RefType; } }

    internal string _RefType = null;

    /// <summary>
    /// Returns whether the reference digest is correct.
    /// </summary>
    public bool DigestValid { get { return _DigestValid; } }
    /// <summary>
    /// Defaults to false, so an unset value reads as a failed digest.
    /// </summary>
    internal bool _DigestValid = false;

  }

  #endregion
}
