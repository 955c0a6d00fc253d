using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormStartTransfer"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormStartTransfer"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormStartTransferEventArgs : System.EventArgs {
internal string Charset;

  // <summary>
  ///   Describes the direction of the data.
  // </summary>
  // <remarks>
  ///   A numeric value indicating the direction of the transfer.
  /// </remarks>
  public int Direction {
    get { return _Direction; }
  }
  /// <summary>
  /// The same numeric code as in the Transfer and EndTransfer events for the same transfer.
  /// </summary>
  internal int _Direction;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormStartTransferEventArgs() { }
} // WebFormStartTransferEventArgs
} // nsoftware.IPWorks
