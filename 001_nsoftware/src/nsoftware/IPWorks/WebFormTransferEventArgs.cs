using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormTransfer"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormTransfer"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormTransferEventArgs : System.EventArgs {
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
  internal int _Direction;

  // <summary>
  ///   The total number of bytes sent or received to the destination.
  // </summary>
  // <remarks>
  ///   For as long as the transfer is ongoing, BytesTransferred will track the total number
  ///   of bytes given or received from the destination.
  /// </remarks>
  public long BytesTransferred {
    get { return _BytesTransferred; }
  }
  /// <summary>
  /// A long, so counts above about 2 GB do not overflow. It is the running total, not this chunk's
  /// size.
  /// </summary>
  internal long _BytesTransferred;

  // <summary>
  ///   The percent of the transfer that is complete.
  // </summary>
  // <remarks>
  ///   For as long as the transfer is ongoing, PercentDone will track the percent of the
  ///   transfer that is complete.
  /// </remarks>
  public int PercentDone {
    get { return _PercentDone; }
  }
  /// <summary>
  /// An int percentage, 0 to 100.
  /// </summary>
  internal int _PercentDone;

  // <summary>
  ///   The text that was sent or received.
  // </summary>
  // <remarks>
  ///   This is the text that was sent or received.
  /// </remarks>
  public string Text {
	get {
      // Decoded from TextB with Charset on every read. Binary data may not survive conversion to
      // text.
      return Asn1Support.EncodingHelper.ToText(TextB, Charset);
	}
  }
  public byte[] TextB {
    get { return _TextB; }
  }
  /// <summary>
  /// The chunk's raw bytes, returned without a copy by TextB.
  /// </summary>
  internal byte[] _TextB;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormTransferEventArgs() { }
} // WebFormTransferEventArgs
} // nsoftware.IPWorks
