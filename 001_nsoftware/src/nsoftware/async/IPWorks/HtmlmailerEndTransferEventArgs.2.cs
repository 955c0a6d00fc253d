using System;

namespace nsoftware.async.IPWorks {
  #pragma warning disable CS1591, CS0067

  /// <summary>Information about the completed part upload or download. Returned by the OnEndTransfer event.</summary>
  public class HtmlmailerEndTransferEventArgs : EventArgs {
    #region Private Fields


    #endregion

    #region Constructors
    public HtmlmailerEndTransferEventArgs() {
    }


    #endregion

    #region Parameters

    /// <summary>
    /// Communication direction.
    /// </summary>
    public int Direction {
      get {
        // Direction is read-only to handlers and is filled in through the internal field, which
        // defaults to 0.
        return _Direction;
      }
    }
    internal string Charset = null;
    internal int _Direction = 0;

    #endregion
  }

  #pragma warning restore CS1591, CS0067
}
