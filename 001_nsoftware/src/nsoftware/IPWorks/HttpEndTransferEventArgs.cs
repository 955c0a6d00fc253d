using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for EndTransfer.</summary>
  public class HttpEndTransferEventArgs : EventArgs {
    /// <summary>Indicates the direction of the data. 0 (Download) means the data was received from the server. 1 (Upload) means the data was sent to the server.</summary>
    public int Direction { 
      // Only 0 and 1 are described; no other value is documented.
      get { return _Direction; }
    }

    internal string Charset = null;
    /// <summary>
    /// Defaults to 0, which reads as Download when left unset.
    /// </summary>
    internal int _Direction = 0;
  }

}
