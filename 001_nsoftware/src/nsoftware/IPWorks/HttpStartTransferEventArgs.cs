using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for StartTransfer.</summary>
  public class HttpStartTransferEventArgs : EventArgs {
    /// <summary>Indicates the direction of the data. 0 (Download) means the data will be received from the server. 1 (Upload) means the data will be sent to the server.</summary>
    public int Direction { 
      // Defaults to 0 (Download) when unset.
      get { return _Direction; }
    }

    internal string Charset = null;
    /// <summary>
    /// Only 0 and 1 carry a documented meaning.
    /// </summary>
    internal int _Direction = 0;
  }

}
