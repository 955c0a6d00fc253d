/*
 * Event data holding an error code and description; callers can only read them, while code in the
 * same assembly sets them through the internal fields.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class IpmonitorErrorEventArgs : EventArgs  {
    #region Properties

    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    public string Description {
      get {
        return _Description;
      }
    }
    #endregion
    #region Fields

    internal string Charset = null;

    /// <summary>
    /// Backing values stay zero and null until assigned.
    /// </summary>
    internal int _ErrorCode = 0;
    internal string _Description = null;
    #endregion
    #region Constructors.

    public IpmonitorErrorEventArgs() {

    }
    #endregion
  } // class IpmonitorErrorEventArgs
} // namespace nsoftware.async.IPWorks
