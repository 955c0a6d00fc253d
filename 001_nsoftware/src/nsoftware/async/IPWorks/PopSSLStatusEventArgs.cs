/*
 * Event data carrying one SSL status message, readable by handlers and assigned only by code in
 * this assembly.
 */
using System;

namespace nsoftware.@async.IPWorks {
#region PopSSLStatusEventArgs
public class PopSSLStatusEventArgs : EventArgs {
  
  #region Properties
  internal string _Message = null;
  public string Message {
    get { return _Message; }
  }
  internal string Charset = null;
  #endregion

  #region Constructor
  public PopSSLStatusEventArgs() {}
  #endregion

}
#endregion

}
