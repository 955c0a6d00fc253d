using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormHeader"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormHeader"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormHeaderEventArgs : System.EventArgs {
internal string Charset;

  // <summary>
  ///   The header field.
  // </summary>
  // <remarks>
  ///   This parameter contains the name of the header field. Examples of this field are
  ///   Date, Server, etc.
  /// </remarks>
  public string Field {
    get { return _Field; }
  }
  /// <summary>
  /// One header per event, so a response with many headers raises this event many times.
  /// </summary>
  internal string _Field;

  // <summary>
  ///   The value of the header field.
  // </summary>
  // <remarks>
  ///   This parameter contains the value portion of the HTTP header line. This is a
  ///   convenient way of accessing the most used fields without having to parse the entire
  ///   HTTP Headers property manually.
  /// </remarks>
  public string Value {
    get { return _Value; }
  }
  /// <summary>
  /// Only the value part of the header line; the field name is in Field.
  /// </summary>
  internal string _Value;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormHeaderEventArgs() { }
} // WebFormHeaderEventArgs
} // nsoftware.IPWorks
