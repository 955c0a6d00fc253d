using System;

namespace nsoftware.InEDI {
  /// <summary>
  /// Raised once per header field; both values stay null unless the component assigns them.
  /// </summary>
  public class As1receiverHeaderEventArgs : EventArgs {

    ///<summary>The header field name being returned.</summary>
    public string Field { 
      get {
        return _Field;
      }
    }
    internal string _Field = null;

    ///<summary>The header field value being returned.</summary>
    public string Value { 
      get {
        return _Value;
      }
    }
    internal string _Value = null;

    public As1receiverHeaderEventArgs() {}
    internal string Charset = null;
  }
}
