/*
 * Event data holding a single SSL status message, readable through Message; Charset is stored but
 * not read here.
 */
using System;

namespace nsoftware.IPWorks {
  public class GRPCSSLStatusEventArgs : EventArgs
  {
    
    internal string Charset;

    internal string _Message;
    
    /// <summary>
    /// The status message.
    /// </summary>
    /// 
    public string Message {
      get {
        return _Message;
      }
    }

  }
}
