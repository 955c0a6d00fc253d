using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormEndTransfer"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormEndTransfer"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormEndTransferEventArgs : System.EventArgs {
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
  /// A numeric code with no named values here. Compare it with the Direction in StartTransfer and
  /// Transfer events.
  /// </summary>
  internal int _Direction;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormEndTransferEventArgs() { }
} // WebFormEndTransferEventArgs
} // nsoftware.IPWorks
