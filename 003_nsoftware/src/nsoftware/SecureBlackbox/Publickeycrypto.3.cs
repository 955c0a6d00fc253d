namespace nsoftware.SecureBlackbox {
using System;
using System.Windows.Forms;
using System.ComponentModel;
using sbx220w;

/// <summary>   Implements the PublickeycryptoSupercore Event Arguments.  </summary>
public class PublickeycryptoSupercoreInterceptEventArgs : EventArgs {
  /// <summary>   Gets the operation identifier. </summary>
  /// <value> The operation identifier. </value>
  public int OpId { get { return _opId; } }
  /// <summary>
  /// Left at zero until the owning component fills it in before raising the event.
  /// </summary>
  internal int _opId;

  /// <summary>   Gets the identifier. </summary>
  /// <value> The identifier. </value>
  public String Id { get { return _id; } }
  /// <summary>
  /// Stays null unless the component supplies an identifier for the intercepted operation.
  /// </summary>
  internal String _id = null;

  /// <summary>   Gets the object. </summary>
  /// <value> The object. </value>
  public Object Obj { get { return _obj; } }
  /// <summary>
  /// May be null; handlers should check before use.
  /// </summary>
  internal Object _obj = null;

  #region "Event Arg Accessors"
  /// <summary>
  /// The only writable member here, so a handler can set the charset the component uses for this
  /// call.
  /// </summary>
  internal String _charset = null;
  /// <summary>   Gets or sets the charset. </summary>
  /// <value> The charset. </value>
  public String Charset { get { return _charset; } set {_charset = value;} } 
  #endregion

  /// <summary>   Default constructor. </summary>
  public PublickeycryptoSupercoreInterceptEventArgs()
  {
  }
}
/// <summary>   Implements the PublickeycryptoError Event Arguments.  </summary>
public class PublickeycryptoErrorEventArgs : EventArgs {
  /// <summary>   Gets the error code. </summary>
  /// <value> The error code. </value>
  public int ErrorCode { get { return _ErrorCode; } }
  /// <summary>
  /// Zero until the component assigns the reported error code.
  /// </summary>
  internal int _ErrorCode = 0;

  /// <summary>   Gets the description. </summary>
  /// <value> The description. </value>
  public String Description { get { return _Description; } }
  internal String _Description = null;

  #region "Event Arg Accessors"
  /// <summary>
  /// A plain internal field rather than a property, so handlers never see or change it.
  /// </summary>
  internal String Charset = null;
  #endregion

  /// <summary>   Default constructor. </summary>
  public PublickeycryptoErrorEventArgs()
  {
  }
}
/// <summary>   Implements the PublickeycryptoNotification Event Arguments.  </summary>
public class PublickeycryptoNotificationEventArgs : EventArgs {
  /// <summary>   Gets the identifier of the event. </summary>
  /// <value> Type of the event. </value>
  public String EventID { get { return _EventID; } }
  /// <summary>
  /// Null until the component sets it before raising the notification.
  /// </summary>
  internal String _EventID = null;

  /// <summary>   Gets the event parameter. </summary>
  /// <value> The message. </value>
  public String EventParam { get { return _EventParam; } }
  internal String _EventParam = null;

  #region "Event Arg Accessors"
  /// <summary>
  /// Internal only, as in the error arguments; it is not exposed to handlers.
  /// </summary>
  internal String Charset = null;
  #endregion

  /// <summary>   Default constructor. </summary>
  public PublickeycryptoNotificationEventArgs()
  {
  }
}

}
