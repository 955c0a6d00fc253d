/*
 * Exposes an operation number, an identifier and an untyped object to handlers; here Charset is a
 * public property with a setter, so handlers can change it.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerSupercoreInterceptEventArgs : System.EventArgs {

  
  

  internal int _opId;
  public int OpId { get { return _opId; } }
  public string Id { get { return _id; } }
  /// <summary>
  /// Typed as object, so a handler must cast it before use.
  /// </summary>
  public object Obj { get { return _obj; } }
  public string Charset { get { return _charset; } set { _charset = value; } }
  internal string _charset = null;
  internal string _id = null;
  internal object _obj = null;

  public MessagesignerSupercoreInterceptEventArgs() {}
}

}
